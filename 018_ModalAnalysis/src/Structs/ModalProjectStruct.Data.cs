using System;
using System.Collections.Generic;
using System.Linq;
using QUAVIREX.Common;
using QUAVIREX.Modal.Calculations;

namespace QUAVIREX.Modal.Structs
{
    /// <summary>
    /// The project's data as the plots and the stability analysis read it. Each sample holds a
    /// recording (its locations' optical motion, one value per camera frame, in mils) and a DAQ
    /// record (volts at AnalysisSampleRate, with the camera's sync pulse per frame). The DAQ data
    /// is brought to engineering units through the channels' sensitivities (N or lbf, g) and to
    /// the camera's rate by averaging each frame's ADC samples from the first sync pulse on, so
    /// that the two line up frame by frame. A derived measurement's FRF is the averaged cross
    /// spectrum of response and input over the input's averaged auto spectrum (H1), with its
    /// coherence, over all samples, after the template's windows.
    /// </summary>
    public partial class ModalProjectStruct
    {
        private const double MM_PER_MIL = 0.0254;

        #region Sample records

        private List<ModalRecord> Records
        {
            get { return ModalTemplate.ModalDataContainer ?? new List<ModalRecord>(); }
        }

        private double DaqRate
        {
            get { return DataAcquisition.AnalysisSampleRate > 0 ? DataAcquisition.AnalysisSampleRate : ActualFramerate; }
        }

        /// <summary>
        /// DAQ channel of a DAQ location: the stimulus (force) or the reference channel.
        /// </summary>
        private int DaqChannelOf(MeasurementLocationStruct loc)
        {
            if (loc.ItemType == ItemType.Input)
                return DataAcquisition.StimulusChannelNumber;
            if (loc.ItemType == ItemType.MOTION_REFERENCE)
                return DataAcquisition.ReferenceChannelNumber;
            return -1;
        }

        /// <summary>
        /// A sample's DAQ channel in engineering units, as the DAQ classes give them (N or lbf, g),
        /// null when the sample has no such channel.
        /// </summary>
        private double[] DaqRecord(int sample, int channel)
        {
            DaqStream stream = Records[sample].DaqStream;
            double[] record;
            if (channel < 0 || stream == null || stream.Data == null || !stream.Data.TryGetValue(channel, out record) || record == null)
                return null;
            return record;
        }

        /// <summary>
        /// DAQ sample indexes at which the sync rises through the middle of its range: the start
        /// of each camera frame.
        /// </summary>
        private static List<int> SyncEdges(double[] sync)
        {
            List<int> edges = new List<int>();
            if (sync == null || sync.Length < 2)
                return edges;
            double level = (sync.Min() + sync.Max()) / 2.0;
            if (sync.Max() - sync.Min() <= 0)
                return edges;
            for (int i = 1; i < sync.Length; i++)
            {
                if (sync[i - 1] < level && sync[i] >= level)
                    edges.Add(i);
            }
            return edges;
        }

        /// <summary>
        /// A DAQ record at the camera's rate: each frame the mean of its ADC samples, from the
        /// first sync pulse (frame 0 of the recording) on.
        /// </summary>
        private double[] ToCameraRate(double[] daq, int sample)
        {
            if (daq == null || DaqRate <= ActualFramerate)
                return daq;
            List<int> edges = SyncEdges(Records[sample].DaqStream.Sync);
            int start = edges.Count > 0 ? edges[0] : 0;
            return ModalCalculationContainer.DownsampleData(DaqRate, ActualFramerate, daq, start);
        }

        /// <summary>
        /// Frames to drop at the start of a sample so that its trigger lines up with the earliest
        /// one (aligned data).
        /// </summary>
        private int AlignmentShift(int sample)
        {
            int trigger = Records[sample].DaqStream != null ? Records[sample].DaqStream.TriggerFrame : -1;
            if (!ModalTemplate.HaveAlignedData || trigger < 0)
                return 0;
            return Math.Max(0, trigger - ModalTemplate.MinTriggerFrame);
        }

        private static double[] Skip(double[] data, int count)
        {
            if (data == null || count <= 0)
                return data;
            return data.Skip(Math.Min(count, data.Length)).ToArray();
        }

        /// <summary>
        /// One sample of a measurement in display units (mm or in, N or lbf, g) with its sample
        /// interval: an optical axis per frame; a DAQ channel per frame, or per ADC sample when raw
        /// (and not aligned). Null when the sample holds none.
        /// </summary>
        private (double[] data, double deltaTime) SampleData(MeasurementStruct meas, int sample, bool aligned, bool raw)
        {
            MeasurementLocationStruct loc = FindMeasurementLocation(meas.ParentId);
            if (loc == null || sample < 0 || sample >= Records.Count)
                return (null, 0);

            int shift = aligned ? AlignmentShift(sample) : 0;
            if (loc.ItemType == ItemType.OpticalMeasurementLocation)
            {
                if (sample >= loc.OpticalTriaxes.Count || loc.OpticalTriaxes[sample] == null)
                    return (null, 0);
                double[] mils = loc.OpticalTriaxes[sample].GetAxis(meas.Orientation);
                if (mils == null)
                    return (null, 0);
                double scale = UnitSystem == enUnitSystem.US ? 1.0 / 1000.0 : MM_PER_MIL;
                return (Skip(mils.Select(v => v * scale).ToArray(), shift), 1.0 / ActualFramerate);
            }

            double[] daq = DaqRecord(sample, DaqChannelOf(loc));
            if (daq == null)
                return (null, 0);
            if (raw && !aligned)
                return (daq, 1.0 / DaqRate);
            return (Skip(ToCameraRate(daq, sample), shift), 1.0 / ActualFramerate);
        }

        private string UnitsOf(MeasurementStruct meas)
        {
            MeasurementLocationStruct loc = FindMeasurementLocation(meas.ParentId);
            if (loc != null && loc.ItemType == ItemType.Input)
                return UnitSystem == enUnitSystem.US ? "lbf" : "N";
            if (loc != null && loc.ItemType == ItemType.MOTION_REFERENCE)
                return "g";
            return UnitSystem == enUnitSystem.US ? "in" : "mm";
        }

        private enAmplitudeUnits AmplitudeUnitsOf(MeasurementStruct meas)
        {
            MeasurementLocationStruct loc = FindMeasurementLocation(meas.ParentId);
            if (loc != null && loc.ItemType == ItemType.Input)
                return enAmplitudeUnits.AForce;
            if (loc != null && loc.ItemType == ItemType.MOTION_REFERENCE)
                return enAmplitudeUnits.Acceleration;
            return enAmplitudeUnits.Displacement;
        }

        #endregion

        #region Windows

        /// <summary>
        /// The force window of InputWindowParameter percent (USER_DEFINED, FORCE), or none.
        /// </summary>
        private double[] InputWindow(int length)
        {
            WindowProperties wp = ModalTemplate.WindowProperties;
            if (length < 2 || (wp.InputWindowType != InputWindowType.USER_DEFINED && wp.InputWindowType != InputWindowType.FORCE))
                return null;
            return ModalCalculationContainer.MakeForceWindow(length, wp.InputWindowParameter);
        }

        /// <summary>
        /// The exponential window decaying to OutputWindowParameter percent (EXPONENTIAL,
        /// USER_DEFINED), the input's window (INPUT_TYPE_DERIVED), or none.
        /// </summary>
        private double[] OutputWindow(int length)
        {
            WindowProperties wp = ModalTemplate.WindowProperties;
            if (length < 2)
                return null;
            switch (wp.OutputWindowType)
            {
                case OutputWindowType.EXPONENTIAL:
                case OutputWindowType.USER_DEFINED:
                    return wp.OutputWindowParameter > 0 ? ModalCalculationContainer.MakeExponentialWindow(length, wp.OutputWindowParameter) : null;
                case OutputWindowType.INPUT_TYPE_DERIVED:
                    return InputWindow(length);
            }
            return null;
        }

        /// <summary>
        /// The window a measurement's records get: the input window on the force, the response
        /// window on everything else.
        /// </summary>
        private double[] WindowFor(MeasurementStruct meas, int length)
        {
            return AmplitudeUnitsOf(meas) == enAmplitudeUnits.AForce ? InputWindow(length) : OutputWindow(length);
        }

        private static double[] Apply(double[] data, double[] window)
        {
            if (data == null || window == null)
                return data;
            double[] result = new double[data.Length];
            for (int i = 0; i < data.Length; i++)
                result[i] = data[i] * (i < window.Length ? window[i] : 0.0);
            return result;
        }

        /// <summary>
        /// The windows over one sample's records at the camera's rate (ones where none applies).
        /// </summary>
        public ModalWindow ModalWindow
        {
            get
            {
                int length = (int)Math.Round(TotalSampleDuration * ActualFramerate);
                MeasurementStruct force = StimulusMeasLocIndex >= 0 ? MeasurementLocations[StimulusMeasLocIndex].Measurements.FirstOrDefault() : null;
                if (force != null && Records.Count > 0)
                {
                    double[] last = SampleData(force, Records.Count - 1, false, false).data;
                    if (last != null)
                        length = last.Length;
                }
                return new ModalWindow
                {
                    InputWindow = InputWindow(length) ?? Enumerable.Repeat(1.0, Math.Max(length, 0)).ToArray(),
                    OutputWindow = OutputWindow(length) ?? Enumerable.Repeat(1.0, Math.Max(length, 0)).ToArray()
                };
            }
        }

        #endregion

        #region Waveforms and spectra

        /// <summary>
        /// One sample of a measurement (the latest for a sample index below 0), with its sample
        /// interval and units; the force is shown through its window when ApplyWindowToWfrmPlots.
        /// </summary>
        public (float[] data, double deltaTime, string units) GetWaveform(MeasurementStruct meas, int sample, bool aligned, bool rawDaq)
        {
            if (sample < 0)
                sample = Records.Count - 1;
            var (data, deltaTime) = SampleData(meas, sample, aligned, rawDaq);
            if (data == null)
                return (null, 0, UnitsOf(meas));
            if (ApplyWindowToWfrmPlots && AmplitudeUnitsOf(meas) == enAmplitudeUnits.AForce)
                data = Apply(data, InputWindow(data.Length));
            return (data.Select(v => (float)v).ToArray(), deltaTime, UnitsOf(meas));
        }

        /// <summary>
        /// While acquiring: the latest sample, and the ones before it.
        /// </summary>
        public (float[] instant, List<float[]> others, double deltaTime, string units) GetWaveform_Acquire(MeasurementStruct meas, bool aligned, bool rawDaq)
        {
            List<float[]> others = new List<float[]>();
            if (Records.Count == 0)
                return (null, others, 0, UnitsOf(meas));
            for (int i = 0; i < Records.Count - 1; i++)
            {
                float[] data = GetWaveform(meas, i, aligned, rawDaq).data;
                if (data != null)
                    others.Add(data);
            }
            var (instant, deltaTime, units) = GetWaveform(meas, Records.Count - 1, aligned, rawDaq);
            return (instant, others, deltaTime, units);
        }

        /// <summary>
        /// Amplitude spectrum of one sample of a measurement through its window (for a sample
        /// index below 0 the magnitudes averaged over all samples), from 0 Hz, in its units or dB.
        /// </summary>
        public (float[] spectrum, double deltaFreq, string units) GetSpectrum(MeasurementStruct meas, bool decibels, int sample, bool aligned)
        {
            List<double[]> records = new List<double[]>();
            for (int i = 0; i < Records.Count; i++)
            {
                if (sample >= 0 && i != sample)
                    continue;
                double[] data = SampleData(meas, i, aligned, false).data;
                if (data != null && data.Length >= 2)
                    records.Add(data);
            }
            if (records.Count == 0)
                return (null, 0, UnitsOf(meas));

            int length = records.Min(x => x.Length);
            records = records.Select(x => Apply(x.Take(length).ToArray(), WindowFor(meas, length))).ToList();
            double[] magnitude = ModalCalculationContainer.CalculateFFT(records, true).magnitude;
            string units = UnitsOf(meas);
            if (decibels)
            {
                magnitude = ModalCalculationContainer.ConvertToLog(magnitude);
                units = "dB " + units;
            }
            return (magnitude.Select(v => (float)v).ToArray(), ActualFramerate / length, units);
        }

        /// <summary>
        /// The DAQ records of the force (Input) or reference location: raw at the DAQ's rate, or
        /// (Displacement, OptAligned, DaqAligned) at the camera's, for the samples asked for; with
        /// the sample interval.
        /// </summary>
        public (List<double[]> data, double deltaTime) GetDAQData(ItemType itemType, enDaqDataForm form, enReturnSamples which, int sample)
        {
            int locIndex = FindLocationIndex(itemType);
            MeasurementStruct meas = locIndex >= 0 ? MeasurementLocations[locIndex].Measurements.FirstOrDefault() : null;
            List<double[]> data = new List<double[]>();
            if (meas == null)
                return (data, 0);

            double deltaTime = 0;
            foreach (int i in SampleIndexes(which, sample))
            {
                var (record, dt) = SampleData(meas, i, form == enDaqDataForm.DaqAligned, form == enDaqDataForm.Raw);
                if (record != null)
                {
                    data.Add(record);
                    deltaTime = dt;
                }
            }
            return (data, deltaTime);
        }

        /// <summary>
        /// The sync records of the samples asked for, at the DAQ's rate.
        /// </summary>
        public (List<double[]> data, double deltaTime) GetDAQSyncData(enReturnSamples which)
        {
            List<double[]> data = new List<double[]>();
            foreach (int i in SampleIndexes(which, 0))
            {
                double[] sync = Records[i].DaqStream != null ? Records[i].DaqStream.Sync : null;
                if (sync != null)
                    data.Add(sync);
            }
            return (data, 1.0 / DaqRate);
        }

        private IEnumerable<int> SampleIndexes(enReturnSamples which, int sample)
        {
            int count = Records.Count;
            switch (which)
            {
                case enReturnSamples.Single:
                    if (sample >= 0 && sample < count)
                        yield return sample;
                    break;
                case enReturnSamples.Latest:
                    if (count > 0)
                        yield return count - 1;
                    break;
                case enReturnSamples.AllButLatest:
                    for (int i = 0; i < count - 1; i++)
                        yield return i;
                    break;
                default:
                    for (int i = 0; i < count; i++)
                        yield return i;
                    break;
            }
        }

        #endregion

        #region Derived measurements' calculations

        /// <summary>
        /// The input (denominator) and response (numerator) records of a derived measurement, one
        /// pair per sample that holds both (only the given sample when it is 0 or more), cut to one
        /// length and windowed.
        /// </summary>
        private (List<double[]> x, List<double[]> y) DerivedRecords(DerivedMeasurement dm, bool aligned, int onlySample = -1)
        {
            List<double[]> x = new List<double[]>();
            List<double[]> y = new List<double[]>();
            if (dm.Numerator == null || dm.Denominator == null)
                return (x, y);
            for (int i = 0; i < Records.Count; i++)
            {
                if (onlySample >= 0 && i != onlySample)
                    continue;
                double[] input = SampleData(dm.Denominator, i, aligned, false).data;
                double[] response = SampleData(dm.Numerator, i, aligned, false).data;
                if (input != null && response != null)
                {
                    x.Add(input);
                    y.Add(response);
                }
            }
            if (x.Count == 0)
                return (x, y);

            int length = Math.Min(x.Min(r => r.Length), y.Min(r => r.Length));
            if (length < 4)
                return (new List<double[]>(), new List<double[]>());
            double[] inputWindow = WindowFor(dm.Denominator, length);
            double[] responseWindow = WindowFor(dm.Numerator, length);
            return (x.Select(r => Apply(r.Take(length).ToArray(), inputWindow)).ToList(),
                    y.Select(r => Apply(r.Take(length).ToArray(), responseWindow)).ToList());
        }

        /// <summary>
        /// Calculates a derived measurement's FRF, coherence and stability fit over all samples
        /// (aligned ones into AltCalcContainer). A measurement that already has its data keeps it
        /// unless recalcOrVerbose. Without data the container stays empty; when the stability fit
        /// fails, the FRF is still had from GetFRFMagnitude.
        /// </summary>
        public void CalculateDerivedMeasData(DerivedMeasurement dm, bool calculateStabilityPlotData = true, bool recalcOrVerbose = false, bool setAlignedData = false)
        {
            ModalCalculationContainer existing = setAlignedData ? dm.AltCalcContainer : dm.CalcContainer;
            if (existing != null && !recalcOrVerbose)
                return;

            ModalCalculationContainer calc = null;
            var (x, y) = DerivedRecords(dm, setAlignedData);
            if (x.Count > 0)
            {
                StabilityProperties sp = StabilityProperties;
                double maxFrequency = sp.MaxFrequency > 0 ? Math.Min(sp.MaxFrequency, ActualFmax) : ActualFmax;
                double minFrequency = Math.Min(Math.Max(sp.MinFrequency, 0), maxFrequency);
                try
                {
                    calc = new ModalCalculationContainer(_logger, x, y, ActualFramerate, minFrequency, maxFrequency,
                        sp.MinOrder, sp.MaxOrder, sp.PoleTolerance, sp.RepeatedPoles, sp.FrequencyTolerance, sp.DampingTolerance,
                        AmplitudeUnitsOf(dm.Numerator), AmplitudeUnitsOf(dm.Numerator),
                        AmplitudeUnitsOf(dm.Denominator), AmplitudeUnitsOf(dm.Denominator),
                        sp.ModeShapeGroupingTolerance, InputMode == InputMode.Operational, PolarCalcs, FilterFRF, JointFit);
                }
                catch (Exception)
                {
                    calc = null;
                }
            }

            if (setAlignedData)
                dm.AltCalcContainer = calc;
            else
                dm.CalcContainer = calc;
        }

        /// <summary>
        /// Calculates every derived measurement again (and its aligned data when there is some),
        /// then the mode shapes they give.
        /// </summary>
        public void CalculateAllDerivedMeasData()
        {
            foreach (DerivedMeasurement dm in ModalTemplate.DerivedMeasurements)
            {
                CalculateDerivedMeasData(dm, true, true, false);
                if (ModalTemplate.HaveAlignedData)
                    CalculateDerivedMeasData(dm, true, true, true);
            }
            DetermineModeShapes(false);
            if (ModalTemplate.HaveAlignedData)
                DetermineModeShapes(true);
        }

        /// <summary>
        /// FRF magnitude of a derived measurement over all samples, from 0 Hz, with its form and
        /// units (or dB); null without data.
        /// </summary>
        public (double[] magnitude, double deltaFreq, string frfForm, string units) GetFRFMagnitude(DerivedMeasurement dm, bool decibels, bool aligned)
        {
            var (form, units) = GetFRFUnitStrings(AmplitudeUnitsOf(dm.Numerator), AmplitudeUnitsOf(dm.Denominator), decibels);
            ModalCalculationContainer calc = Container(dm, aligned);
            double[] magnitude;
            double deltaFreq;
            if (calc != null)
            {
                magnitude = calc.FRFMagnitude;
                deltaFreq = calc.DeltaFreq;
            }
            else
            {
                var (x, y) = DerivedRecords(dm, aligned && ModalTemplate.HaveAlignedData);
                if (x.Count == 0)
                    return (null, 0, form, units);
                (magnitude, deltaFreq) = FrfMagnitude(dm, x, y);
            }
            return (decibels ? ModalCalculationContainer.ConvertToLog(magnitude) : magnitude, deltaFreq, form, units);
        }

        /// <summary>
        /// While acquiring: the FRF of the latest sample alone, and over all samples so far.
        /// </summary>
        public (double[] instant, double[] average, double deltaFreq, string frfForm, string units) GetFRFMagnitude_Acquire(DerivedMeasurement dm, bool decibels)
        {
            var (form, units) = GetFRFUnitStrings(AmplitudeUnitsOf(dm.Numerator), AmplitudeUnitsOf(dm.Denominator), decibels);
            var (x, y) = DerivedRecords(dm, false, Records.Count - 1);
            if (x.Count == 0)
                return (null, null, 0, form, units);
            var (instant, deltaFreq) = FrfMagnitude(dm, x, y);
            var (xAll, yAll) = DerivedRecords(dm, false);
            double[] average = xAll.Count > 1 ? FrfMagnitude(dm, xAll, yAll).magnitude : null;
            if (decibels)
            {
                instant = ModalCalculationContainer.ConvertToLog(instant);
                average = average != null ? ModalCalculationContainer.ConvertToLog(average) : null;
            }
            return (instant, average, deltaFreq, form, units);
        }

        /// <summary>
        /// FRF phase in degrees (unwrapped when asked), from 0 Hz.
        /// </summary>
        public (double[] phase, double deltaFreq, string units) GetFRFPhase(DerivedMeasurement dm, bool unwrap, bool aligned)
        {
            ModalCalculationContainer calc = Container(dm, aligned);
            if (calc == null)
                return (null, 0, "Degrees");
            double[] phase = unwrap ? ModalCalculationContainer.UnwrapPhase(calc.FRFPhase) : calc.FRFPhase;
            return (phase.Select(p => p * 180.0 / Math.PI).ToArray(), calc.DeltaFreq, "Degrees");
        }

        /// <summary>
        /// Coherence of a derived measurement over all samples, from 0 Hz.
        /// </summary>
        public (double[] coherence, double deltaFreq) GetCoherence(DerivedMeasurement dm, bool aligned)
        {
            ModalCalculationContainer calc = Container(dm, aligned);
            if (calc != null)
                return (calc.Coherence, calc.DeltaFreq);
            var (x, y) = DerivedRecords(dm, aligned && ModalTemplate.HaveAlignedData);
            if (x.Count == 0)
                return (null, 0);
            return CoherenceMagnitude(dm, x, y);
        }

        /// <summary>
        /// While acquiring: the coherence over the samples so far.
        /// </summary>
        public (double[] coherence, double deltaFreq) GetCoherence_Acquire(DerivedMeasurement dm)
        {
            var (x, y) = DerivedRecords(dm, false);
            if (x.Count == 0)
                return (null, 0);
            return CoherenceMagnitude(dm, x, y);
        }

        /// <summary>
        /// The FRF's form (after the response: compliance, mobility, accelerance; a ratio of two
        /// responses is a transmissibility) and its units.
        /// </summary>
        public (string form, string units) GetFRFUnitStrings(enAmplitudeUnits numeratorUnits, enAmplitudeUnits denominatorUnits, bool decibels)
        {
            string form;
            if (denominatorUnits != enAmplitudeUnits.AForce)
                form = "Transmissibility";
            else if (numeratorUnits == enAmplitudeUnits.Acceleration)
                form = "Accelerance";
            else if (numeratorUnits == enAmplitudeUnits.Velocity)
                form = "Mobility";
            else
                form = "Compliance";

            string units = UnitName(numeratorUnits) + "/" + UnitName(denominatorUnits);
            return (form, decibels ? "dB " + units : units);
        }

        private string UnitName(enAmplitudeUnits units)
        {
            bool us = UnitSystem == enUnitSystem.US;
            switch (units)
            {
                case enAmplitudeUnits.AForce:
                    return us ? "lbf" : "N";
                case enAmplitudeUnits.Acceleration:
                    return "g";
                case enAmplitudeUnits.Velocity:
                    return us ? "in/s" : "mm/s";
            }
            return us ? "in" : "mm";
        }

        private ModalCalculationContainer Container(DerivedMeasurement dm, bool aligned)
        {
            bool useAligned = aligned && ModalTemplate.HaveAlignedData;
            if ((useAligned ? dm.AltCalcContainer : dm.CalcContainer) == null)
                CalculateDerivedMeasData(dm, true, false, useAligned);
            return useAligned ? dm.AltCalcContainer : dm.CalcContainer;
        }

        private (double[] magnitude, double deltaFreq) FrfMagnitude(DerivedMeasurement dm, List<double[]> x, List<double[]> y)
        {
            return ModalCalculationContainer.GetFRFMag(x, y, ActualFramerate,
                AmplitudeUnitsOf(dm.Numerator), AmplitudeUnitsOf(dm.Numerator),
                AmplitudeUnitsOf(dm.Denominator), AmplitudeUnitsOf(dm.Denominator),
                InputMode == InputMode.Operational, PolarCalcs);
        }

        private (double[] coherence, double deltaFreq) CoherenceMagnitude(DerivedMeasurement dm, List<double[]> x, List<double[]> y)
        {
            return ModalCalculationContainer.GetCoherenceMag(x, y, ActualFramerate,
                AmplitudeUnitsOf(dm.Numerator), AmplitudeUnitsOf(dm.Numerator),
                AmplitudeUnitsOf(dm.Denominator), AmplitudeUnitsOf(dm.Denominator),
                InputMode == InputMode.Operational, PolarCalcs);
        }

        #endregion

        #region Mode shapes

        /// <summary>
        /// The modes that the derived measurements' curve fits found, grouped where their
        /// frequencies lie within ModeShapeGroupingTolerance (a fraction) of each other; each
        /// group's frequency and damping are its members' means, its band reaches a half-power
        /// width beyond its members. User-defined modes stay.
        /// </summary>
        public void DetermineModeShapes(bool aligned)
        {
            List<ModeShape> found = new List<ModeShape>();
            foreach (DerivedMeasurement dm in ModalTemplate.DerivedMeasurements)
            {
                ModalCalculationContainer calc = aligned ? dm.AltCalcContainer : dm.CalcContainer;
                if (calc == null)
                    continue;
                foreach (CalculatedModeShape cms in calc.CalculatedModeShapes)
                    found.Add(new ModeShape(cms.frequency, cms.dampingfactor, cms.frequency, cms.frequency, ModeShapeSource.OpenLayers));
            }

            double tolerance = StabilityProperties.ModeShapeGroupingTolerance;
            List<ModeShape> groups = new List<ModeShape>();
            foreach (ModeShape ms in found.OrderBy(x => x.CenterFrequency))
            {
                ModeShape group = groups.LastOrDefault();
                if (group != null && ms.CenterFrequency - group.ListModeShapes.Last().CenterFrequency <= tolerance * ms.CenterFrequency)
                {
                    group.ListModeShapes.Add(ms);
                }
                else
                {
                    group = new ModeShape(0, 0, 0, 0, ModeShapeSource.OpenLayers);
                    group.ListModeShapes.Add(ms);
                    groups.Add(group);
                }
            }
            foreach (ModeShape group in groups)
            {
                group.CenterFrequency = group.ListModeShapes.Average(x => x.CenterFrequency);
                group.DampingFactor = group.ListModeShapes.Average(x => x.DampingFactor);
                double halfWidth = group.CenterFrequency * group.DampingFactor / 100.0;
                group.MinFrequency = group.ListModeShapes.Min(x => x.CenterFrequency) - halfWidth;
                group.MaxFrequency = group.ListModeShapes.Max(x => x.CenterFrequency) + halfWidth;
            }

            List<ModeShape> target = aligned ? AlignedModeShapes : ModeShapes;
            target.RemoveAll(x => x.Source != ModeShapeSource.UserDefined);
            target.AddRange(groups);
        }

        #endregion

        #region Alignment

        /// <summary>
        /// Finds the frame at which a sample's force first reaches the trigger level (the frame
        /// that the sync pulses count up to that DAQ sample), into its TriggerFrame; without a
        /// force crossing it the pretrigger's end.
        /// </summary>
        public void DaqSampleAlignment(ModalRecord record)
        {
            int sample = Records.IndexOf(record);
            DaqStream stream = record.DaqStream;
            if (stream == null)
                return;

            double[] force = sample >= 0 ? DaqRecord(sample, DataAcquisition.StimulusChannelNumber) : null;
            int triggerSample = -1;
            if (force != null)
            {
                double level = Math.Abs(DataAcquisition.TriggerLevel);
                for (int i = 0; i < force.Length && triggerSample < 0; i++)
                {
                    if (Math.Abs(force[i]) >= level)
                        triggerSample = i;
                }
            }
            if (triggerSample < 0)
            {
                int length = stream.Data != null && stream.Data.Count > 0 ? stream.Data.Values.First().Length : 0;
                triggerSample = (int)(length * DataAcquisition.PreTriggerPercent / (100.0 + DataAcquisition.PreTriggerPercent));
            }

            List<int> edges = SyncEdges(stream.Sync);
            if (edges.Count > 0)
                stream.TriggerFrame = Math.Max(0, edges.Count(e => e <= triggerSample) - 1);
            else
                stream.TriggerFrame = (int)(triggerSample / Math.Max(UpsampleFactor, 1.0));
        }

        /// <summary>
        /// Lines the samples up at their triggers: each sample's data then starts its trigger frame
        /// less the earliest one later. With recalculate, the derived measurements and mode shapes
        /// of the aligned data are calculated.
        /// </summary>
        public void AlignDataSamples(bool recalculate)
        {
            int minTrigger = int.MaxValue;
            foreach (ModalRecord record in Records)
            {
                if (record.DaqStream == null)
                    continue;
                if (record.DaqStream.TriggerFrame < 0)
                    DaqSampleAlignment(record);
                if (record.DaqStream.TriggerFrame >= 0)
                    minTrigger = Math.Min(minTrigger, record.DaqStream.TriggerFrame);
            }
            if (minTrigger == int.MaxValue)
                return;

            ModalTemplate.MinTriggerFrame = minTrigger;
            ModalTemplate.HaveAlignedData = true;

            if (recalculate)
            {
                foreach (DerivedMeasurement dm in ModalTemplate.DerivedMeasurements)
                    CalculateDerivedMeasData(dm, true, true, true);
                DetermineModeShapes(true);
            }
        }

        /// <summary>
        /// Forgets the alignment and what was calculated from it.
        /// </summary>
        public void ResetDataAlignment()
        {
            ModalTemplate.HaveAlignedData = false;
            foreach (DerivedMeasurement dm in ModalTemplate.DerivedMeasurements)
                dm.AltCalcContainer = null;
            AlignedModeShapes.RemoveAll(x => x.Source != ModeShapeSource.UserDefined);
        }

        #endregion
    }
}
