/*
 * Estimates a frequency response function (FRF) and its coherence from paired lists of time
 * records, then passes a selected band of that FRF to a native stability routine and reads the
 * resulting stability chart back from a protobuf file. The constructor drives the pipeline:
 * ComputeFRF fills the bin frequencies, the averaged FRF, the per-record FRFs and the smoothed
 * coherence, and ComputeStability then uses all of them, so that order must hold.
 * ParseStabilityData turns the chart's normalized results into Hz-scaled symbol lists and mode
 * entries that the public properties expose. The static helpers for windows, FFT averaging, phase
 * unwrapping, dB conversion and resampling do not touch instance state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using Google.Protobuf;
using MathNet.Numerics.LinearAlgebra;
using QUAVIREX.Calculations;
using QUAVIREX.Common;
using LorraRex;
using Rdiproto;

namespace QUAVIREX.Modal.Calculations
{
    public partial class ModalCalculationContainer
    {
        /// <summary>
        /// Fixed exchange file under the user's Documents folder. It is static, so every instance
        /// writes the native stability output to the same place and ReadProtoData reads it back
        /// from there.
        /// </summary>
        private static string path =
            Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "tmp.bin");

        /// <summary>
        /// Static, so each new instance replaces the logger seen by all instances.
        /// </summary>
        private static QUAVIREX_log _logger = null;
        /// <summary>
        /// Bin centre frequencies in Hz. Bin j sits at j * fs / recordLength, so index 0 is always
        /// 0 Hz.
        /// </summary>
        private Vector<double> _binFreqs;
        private Vector<Complex> _frfComplex;
        /// <summary>
        /// One FRF vector per input record, in record order. ComputeStability cuts each one to the
        /// same band as the averaged FRF.
        /// </summary>
        private List<Vector<Complex>> _frfMatrix;
        /// <summary>
        /// Coherence after the 3-point moving average in ComputeFRF. It stays null until ComputeFRF
        /// runs.
        /// </summary>
        private double[] _coherence;
        private Vector<Complex> _frfStab;
        private Vector<Complex> _frfReconstructed;
        /// <summary>
        /// Parsed native stability output. It is public and is also read by ParseStabilityData and
        /// ComputeStability after Stability returns.
        /// </summary>
        public stabChartData _stabChartData;
        /// <summary>
        /// Maps the keys "s", "o", "d" and "f" to the symbol lists below. ParseStabilityData
        /// rebuilds it.
        /// </summary>
        private Dictionary<string, List<StabSymbol>> _stabSymbols;
        /// <summary>
        /// The four symbol lists are only appended to. They hold one StabSymbol per frequency the
        /// native chart reports for that category, across all model orders.
        /// </summary>
        private List<StabSymbol> o_symbol_list = new List<StabSymbol>();
        private List<StabSymbol> s_symbol_list = new List<StabSymbol>();
        private List<StabSymbol> d_symbol_list = new List<StabSymbol>();
        private List<StabSymbol> f_symbol_list = new List<StabSymbol>();
        /// <summary>
        /// One entry per selected pole, with frequency in Hz and damping scaled by 100.
        /// </summary>
        private List<CalculatedModeShape> calculated_modeshapes_list = new List<CalculatedModeShape>();

        private double _minFreq;
        private double _maxFreq;
        private double _fs;

        private bool _operational;
        private bool _polarCalcs;
        private bool _filterFRF;
        
        /// <summary>
        /// When true, the native fit uses the per-record FRF matrix jointly, as passed straight
        /// through to ComputeStability.
        /// </summary>
        private bool _jointFRFfit = false;
        private int _startOrder;
        private int _endOrder;
        private double _tolerance;
        private int _repeatedPoles;
        private double _toleranceFreq;
        private double _toleranceDamping;

        private enAmplitudeUnits _numSourceAmpUnit;
        private enAmplitudeUnits _numDesiredAmpUnit;
        private enAmplitudeUnits _denSourceAmpUnit;
        private enAmplitudeUnits _denDesiredAmpUnit;

        private double _msGroupingTolerance;

        #region Public Methods

        /// <summary>
        /// Copies every setting into fields before doing any work, because ComputeFRF and
        /// ComputeStability read the fields rather than their arguments. The FRF and the stability
        /// chart are then computed eagerly, so construction holds all of the heavy numeric and
        /// native work.
        /// </summary>
        public ModalCalculationContainer(QUAVIREX_log logger,
            List<double[]> x,
            List<double[]> y,
            double fs,
            double minFreq,
            double maxFreq,
            int startOrder,
            int endOrder,
            double tolerance,
            int repeatedPoles,
            double toleranceFreq,
            double toleranceDamping,
            enAmplitudeUnits numSourceAmpUnit,
            enAmplitudeUnits numDesiredAmpUnit,
            enAmplitudeUnits denSourceAmpUnit,
            enAmplitudeUnits denDesiredAmpUnit,
            double msGroupingTolerance,
            bool operational = false,
            bool polarCalcs = false,
            bool filterFRF = false,
            bool jointFRFfit = false)
        {
            _logger = logger;
            _stabSymbols = new Dictionary<string, List<StabSymbol>>();
            _minFreq = minFreq;
            _maxFreq = maxFreq;
            _fs = fs;
            _startOrder = startOrder;
            _endOrder = endOrder;
            _tolerance = tolerance;
            _repeatedPoles = repeatedPoles;
            _toleranceFreq = toleranceFreq;
            _toleranceDamping = toleranceDamping;
            _numSourceAmpUnit = numSourceAmpUnit;
            _numDesiredAmpUnit = numDesiredAmpUnit;
            _denSourceAmpUnit = denSourceAmpUnit;
            _denDesiredAmpUnit = denDesiredAmpUnit;
            _msGroupingTolerance = msGroupingTolerance;
            _operational = operational;
            _polarCalcs = polarCalcs;
            _filterFRF = filterFRF;
            _jointFRFfit = jointFRFfit;
            _coherence = null;

            // Must come first. ComputeStability needs _binFreqs, _frfComplex and _frfMatrix, which
            // only this call sets.
            ComputeFRF(x, y, fs);
            ComputeStability();
        }

        public double[] FRFMagnitude
        {
            // Vector.Abs returns a complex vector whose real parts hold the magnitudes, so .Real()
            // extracts them as doubles.
            get { return Vector<Complex>.Abs(_frfComplex).Real().ToArray(); }
        }

        public double[] FRFReconstructed
        {
            get { return Vector<Complex>.Abs(_frfReconstructed).Real().ToArray(); }
        }

        public double[] FRFPhase
        {
            // Complex.Phase is Atan2-based, so values lie in [-π, π] radians. Use UnwrapPhase for
            // a continuous curve.
            get { return _frfComplex.Map(c => c.Phase).ToArray(); }
        }

        public double[] Coherence
        {
            // Returns the internal array itself, not a copy, so a caller that writes to it changes
            // this instance's coherence.
            get { return _coherence; }
        }

        public double[] BinFreqs
        {
            get { return _binFreqs.ToArray(); }
        }

        public double DeltaFreq
        {
            // Bin 1 equals fs / recordLength. For example, fs = 2048 with 4096-sample records
            // gives 0.5 Hz. This needs at least two bins.
            get { return _binFreqs[1]; }
        }

        public Dictionary<string, List<StabSymbol>> StabSymbols
        {
            get { return _stabSymbols; }
        }
        public List<CalculatedModeShape> CalculatedModeShapes
        {
            get { return calculated_modeshapes_list; }
        }

        public enAmplitudeUnits NumAmpUnits
        {
            get { return _numDesiredAmpUnit; }
        }

        public enAmplitudeUnits DenAmpUnits
        {
            get { return _denDesiredAmpUnit; }
        }

        #endregion

        #region Private Methods


        /// <summary>
        /// Chooses between the operational estimator and the ordinary one, stores its outputs in
        /// fields, then smooths the coherence. The raw complex coherence is not kept.
        /// </summary>
        private void ComputeFRF(List<double[]> x, List<double[]> y, double fs)
        {
            Vector<Complex> coh;

            if (_operational)
            {
                var result = quasiEvilFRF(
                    x, y, fs,
                    _numSourceAmpUnit, _numDesiredAmpUnit,
                    _denSourceAmpUnit, _denDesiredAmpUnit,
                    _polarCalcs, _filterFRF);

                _binFreqs = result.Item1;
                _frfComplex = result.Item2;
                _frfMatrix = result.Item3;
                coh = result.Item4;
            }
            else
            {
                var result = FRF(
                    x, y, fs,
                    _numSourceAmpUnit, _numDesiredAmpUnit,
                    _denSourceAmpUnit, _denDesiredAmpUnit,
                    _polarCalcs, _filterFRF);

                _binFreqs = result.Item1;
                _frfComplex = result.Item2;
                _frfMatrix = result.Item3;
                coh = result.Item4;
            }

            // The coherence is a ratio of a squared magnitude to two real autospectra, so its
            // value sits in the real part and the imaginary part is discarded.
            var cohMag = coh.Real().ToArray();
            _coherence = new double[cohMag.Length];

            var winLen = _coherence.Length;

            unsafe
            {
                fixed (double* pCoh = cohMag, pCohOut = _coherence)
                {
                    // Applies a 3-point moving average into _coherence. winLen is passed by
                    // address, so the native call can report the count it wrote.
                    MovingAverageFilter(3, pCoh, (uint) winLen, pCohOut, (uint*) &winLen);
                }
            }
        }

        /// <summary>
        /// A static shortcut that runs the full FRF estimate without filtering and returns only the
        /// magnitude and the bin spacing. It gives the same magnitude the FRFMagnitude property
        /// would give for the same inputs and flags.
        /// </summary>
        public static (double[] magnitude, double freqStep) GetFRFMag(
            List<double[]> x,
            List<double[]> y,
            double fs,
            enAmplitudeUnits numSourceAmpUnit,
            enAmplitudeUnits numDesiredAmpUnit,
            enAmplitudeUnits denSourceAmpUnit,
            enAmplitudeUnits denDesiredAmpUnit,
            bool operational = false,
            bool polarCalcs = false)
        {
            double freqStep;
            if (operational)
            {
                var (binFreqs, frfComplex, frfMatrix, coh) = quasiEvilFRF(
                    x, y, fs,
                    numSourceAmpUnit, numDesiredAmpUnit,
                    denSourceAmpUnit, denDesiredAmpUnit, polarCalcs);

                // The frequency step is read from bin 1, so records must produce at least two
                // bins, which means at least two samples.
                freqStep = binFreqs.ToArray()[1];
                return (Vector<Complex>.Abs(frfComplex).Real().ToArray(), freqStep);
            }

            var (binFreqsN, frfComplexN, frfMatrixN, cohN) = FRF(
                x, y, fs,
                numSourceAmpUnit, numDesiredAmpUnit,
                denSourceAmpUnit, denDesiredAmpUnit, polarCalcs);

            freqStep = binFreqsN.ToArray()[1];
            return (Vector<Complex>.Abs(frfComplexN).Real().ToArray(), freqStep);
        }

        /// <summary>
        /// Calculate the magnitude of the Coherence of the data passed
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        public static (double[] coherence, double freqStep) GetCoherenceMag(
            List<double[]> x,
            List<double[]> y,
            double fs,
            enAmplitudeUnits numSourceAmpUnit,
            enAmplitudeUnits numDesiredAmpUnit,
            enAmplitudeUnits denSourceAmpUnit,
            enAmplitudeUnits denDesiredAmpUnit,
            bool operational = false,
            bool polarCalcs = false)
        {
            double freqStep;

            if (operational)
            {
                var (binFreqs, frfComplex, frfMatrix, coh) = quasiEvilFRF(
                    x, y, fs,
                    numSourceAmpUnit, numDesiredAmpUnit,
                    denSourceAmpUnit, denDesiredAmpUnit, polarCalcs);

                freqStep = binFreqs.ToArray()[1];
                return (Vector<Complex>.Abs(coh).Real().ToArray(), freqStep);
            }

            var (binFreqsN, frfComplexN, frfMatrixN, cohN) = FRF(
                x, y, fs,
                numSourceAmpUnit, numDesiredAmpUnit,
                denSourceAmpUnit, denDesiredAmpUnit, polarCalcs);

            freqStep = binFreqsN.ToArray()[1];
            return (Vector<Complex>.Abs(cohN).Real().ToArray(), freqStep);
        }

        /// <summary>
        /// Bin frequencies and band limits are divided by fs, so SelectFrf works in cycles per
        /// sample. Every per-record FRF is cut with the same limits, so all vectors passed to
        /// Stability have the same length as the averaged band.
        /// </summary>
        private void ComputeStability()
        {
            var selFrfs =
                SelectFrf(_binFreqs / _fs, _frfComplex, _minFreq / _fs, _maxFreq / _fs);

            var freqVect = selFrfs.Item1;
            var frfResponse = selFrfs.Item2;
            var frfExtendedMatrix = new List<Vector<Complex>>();

            foreach (var vect in _frfMatrix)
            {
                var extendedFrf = SelectFrf(_binFreqs / _fs, vect, _minFreq / _fs, _maxFreq / _fs).Item2;
                frfExtendedMatrix.Add(extendedFrf);
            }

            _stabChartData = Stability(freqVect, frfResponse, frfExtendedMatrix, _startOrder, _endOrder, 
                _tolerance, _repeatedPoles, _toleranceFreq, _toleranceDamping, false, _jointFRFfit);

            // Must run after Stability has assigned _stabChartData, because the parse reads its
            // order info and selected poles.
            ParseStabilityData();

            // Copies the chart's protobuf complex lists into MathNet vectors. Frfm feeds the
            // FRFReconstructed property.
            _frfStab = Vector<Complex>.Build.Dense(_stabChartData.Frfnum.Count);
            for (int i = 0; i < _stabChartData.Frfnum.Count; i++)
            {
                _frfStab[i] = new Complex(_stabChartData.Frfnum[i].Re, _stabChartData.Frfnum[i].Im);
            }

            _frfReconstructed = Vector<Complex>.Build.Dense(_stabChartData.Frfm.Count);
            for (int i = 0; i < _stabChartData.Frfm.Count; i++)
            {
                _frfReconstructed[i] = new Complex(_stabChartData.Frfm[i].Re, _stabChartData.Frfm[i].Im);
            }
        }

        /// <summary>
        /// Converts each order's normalized frequencies to Hz by multiplying by _fs. For example,
        /// 0.05 at fs = 1000 becomes 50 Hz, tagged with the order number. It is called once per
        /// instance from ComputeStability.
        /// </summary>
        private void ParseStabilityData()
        {
            foreach (order_info info in _stabChartData.OrderInfo)
            {
                if (info.O.Count > 0)
                {
                    // The -1 fill is overwritten at once by CopyTo, which copies the repeated
                    // protobuf field into a plain array of the same length.
                    var o_array = Enumerable.Repeat(-1.0, info.O.Count).ToArray();
                    info.O.CopyTo(o_array, 0);
                    foreach (var o in o_array)
                    {
                        o_symbol_list.Add(new StabSymbol() { freq = o * _fs, order = info.OrderNum });
                    }
                }
                if (info.S.Count > 0)
                {
                    var s_array = Enumerable.Repeat(-1.0, info.S.Count).ToArray();
                    info.S.CopyTo(s_array, 0);
                    foreach (var s in s_array)
                    {
                        s_symbol_list.Add(new StabSymbol() { freq = s * _fs, order = info.OrderNum });
                    }
                }
                if (info.D.Count > 0)
                {
                    var d_array = Enumerable.Repeat(-1.0, info.D.Count).ToArray();
                    info.D.CopyTo(d_array, 0);
                    foreach (var d in d_array)
                    {
                        d_symbol_list.Add(new StabSymbol() { freq = d * _fs, order = info.OrderNum });
                    }
                }
                if (info.F.Count > 0)
                {
                    var f_array = Enumerable.Repeat(-1.0, info.F.Count).ToArray();
                    info.F.CopyTo(f_array, 0);
                    foreach (var f in f_array)
                    {
                        f_symbol_list.Add(new StabSymbol() { freq = f * _fs, order = info.OrderNum });
                    }
                }
            }
            // The dictionary is cleared before the four keys are added, so Add cannot throw on a
            // duplicate key.
            _stabSymbols.Clear();

            _stabSymbols.Add("s", s_symbol_list);
            _stabSymbols.Add("o", o_symbol_list);
            _stabSymbols.Add("d", d_symbol_list);
            _stabSymbols.Add("f", f_symbol_list);

            // Selected poles and damping factors are paired by index. The damping array must be at
            // least as long as the frequency array.
            if (_stabChartData.SelectedPoles.Count > 0)
            {
                var final_freq_array = Enumerable.Repeat(-1.0, _stabChartData.SelectedPoles.Count).ToArray();
                var final_damping_array = Enumerable.Repeat(-1.0, _stabChartData.SelectedDampingfactor.Count).ToArray();

                _stabChartData.SelectedPoles.CopyTo(final_freq_array, 0);
                _stabChartData.SelectedDampingfactor.CopyTo(final_damping_array, 0);

                for (int i = 0; i < final_freq_array.Length; i++)
                {
                    calculated_modeshapes_list.Add(new CalculatedModeShape()
                    {
                        frequency = final_freq_array[i] * _fs, dampingfactor = final_damping_array[i] * 100
                    });
                }
            }
        }

        /// <summary>
        /// Averages the spectra of all records. The bin count comes from the first record, for
        /// example 1024 samples give 513 bins, and every record's spectrum must have that length.
        /// </summary>
        public static (double[] magnitude, double[] phase) CalculateFFT(List<double[]> dList, bool polarCalcs)
        {
            var sampleSetSize = dList[0].Length / 2 + 1;
            var numSampleSets = dList.Count;
            var newFFT = Vector<Complex>.Build.Dense(sampleSetSize);
            // Polar mode averages magnitudes and phases separately. Phases are averaged as unit
            // phasors, so 170° and -170° average to 180°, where an arithmetic mean would give 0°.
            if (polarCalcs)
            {
                var newFFT_Mag = Vector<double>.Build.Dense(sampleSetSize);
                var newFFT_Phase = Vector<Complex>.Build.Dense(sampleSetSize);
                for (int i = 0; i < numSampleSets; i++)
                {
                    var tempFFT = Vector<Complex>.Build.Dense(Mkl16ToComplex(ComputeFFT(dList[i])));
                    var tempFFTPhase = tempFFT.Map(c => c.Phase);

                    newFFT_Mag += tempFFT.Map(c => c.Magnitude);
                    for (int j = 0; j < newFFT_Phase.Count; j++)
                    {
                        newFFT_Phase[j] += Complex.FromPolarCoordinates(1.0, tempFFTPhase[j]);
                    }
                }

                newFFT_Mag /= numSampleSets;
                // Only the direction of the summed phasors is used. Their length, which shows
                // phase scatter, is dropped.
                var newFFT_Phase_Phase = newFFT_Phase.Map(c => c.Phase);

                for (int i = 0; i < newFFT_Mag.Count; i++)
                {
                    newFFT[i] = Complex.FromPolarCoordinates(newFFT_Mag[i], newFFT_Phase_Phase[i]);
                }
            }
            else
            {
                // Plain mode averages the complex spectra directly, so records with differing
                // phase partly cancel in magnitude.
                for (int i = 0; i < numSampleSets; i++)
                {
                    newFFT += Vector<Complex>.Build.Dense(Mkl16ToComplex(ComputeFFT(dList[i])));
                }

                newFFT /= numSampleSets;
            }

            return (Vector<Complex>.Abs(newFFT).Real().ToArray(), newFFT.Map<double>(c => c.Phase).ToArray());
        }

        #region Stability Calcs

        /// <summary>
        /// Marshals the FRF and per-record FRF matrix into native complex arrays, runs the native
        /// stability routine, which writes its result to the shared file path, and parses that
        /// file. Every row of frfMatrix must have the length of its first row, and fVect0 and frf
        /// must have equal lengths.
        /// </summary>
        private static stabChartData Stability(Vector<double> fVect0, Vector<Complex> frf,
            List<Vector<Complex>> frfMatrix, int start_order, int end_order, double tolerance,
            int repeated_poles, double tolerance_freq, double tolerance_damping,
            bool covariance_weight, bool jointFrfFit)
        {
            MKL_Complex16[] mkl16FrfResponse = ComplexToMKL16(frf.ToArray());

            int freq_vector_size = fVect0.Count;
            int extendedFrfMatRows = frfMatrix.Count;
            int extendedFrfMatColumns = frfMatrix[0].Count;

            // The matrix is flattened row-major: element (row, col) lands at row * columns + col.
            // With 5 columns, row 2, col 1 goes to index 11.
            MKL_Complex16[] mkl16FlatExtendedFrfMat = new MKL_Complex16[extendedFrfMatColumns * extendedFrfMatRows];

            for (int row = 0; row < extendedFrfMatRows; row++)
            {
                MKL_Complex16[] mkl16ExtendedFrfMat = ComplexToMKL16(frfMatrix[row].ToArray());
                for (int col = 0; col < extendedFrfMatColumns; col++)
                {
                    mkl16FlatExtendedFrfMat[extendedFrfMatColumns * row + col].real = mkl16ExtendedFrfMat[col].real;
                    mkl16FlatExtendedFrfMat[extendedFrfMatColumns * row + col].imag = mkl16ExtendedFrfMat[col].imag;
                }
            }

            unsafe
            {
                // The pinned array is a temporary copy from ToArray. It only needs to live for the
                // native call inside this block.
                fixed (double* pFrfFreq = fVect0.ToArray())
                {
                    fixed (MKL_Complex16* pFrf = mkl16FrfResponse, pFrfMatrix = mkl16FlatExtendedFrfMat)
                    {
                        // The number of per-record FRFs is passed as the cols argument and the
                        // band length as numSamples. The covariance weight is always passed as
                        // false here, whatever covariance_weight holds.
                        ComputeStability(path, pFrf, pFrfMatrix, extendedFrfMatRows, pFrfFreq, freq_vector_size,
                            start_order, end_order, tolerance, repeated_poles, tolerance_freq, tolerance_damping,
                            false, jointFrfFit);
                    }
                }
            }

            // Reads back the file the native call just wrote. The path is shared, so the write and
            // the read must stay in this order on one thread.
            return ReadProtoData(path);   
        }

        /// <summary>
        /// Returns null when the protobuf content cannot be parsed. Errors from opening the file
        /// are not caught and reach the caller.
        /// </summary>
        private static stabChartData ReadProtoData(string filename)
        {

            using (Stream input = File.OpenRead(filename))
            {
                try
                {
                    return stabChartData.Parser.ParseFrom(input);
                }
                catch (Exception)
                {
                }

                return null;
            }
        }

        private static (Vector<double>, Vector<Complex>) SelectFrf(Vector<double> f0, Vector<Complex> frf0, double f_start, double f_end)
        {
            // # Take the FRF between indicated frequency interval
            Vector<double> deltaF_start = (f0 - f_start);
            // Each limit is matched to the nearest bin, not the next one inside the band. With a 1
            // Hz step at fs = 1000, limits 10 and 20 Hz give normalized 0.01 and 0.02, bins 10 and
            // 20, and 11 points.
            Vector<double> deltaF_end = (f0 - f_end);
            int frf_ind_start = deltaF_start.AbsoluteMinimumIndex();
            int frf_ind_end = deltaF_end.AbsoluteMinimumIndex();
            int num_points = (frf_ind_end - frf_ind_start + 1);

            // Multiplying by 2π turns cycles per sample into radians per sample, so the native fit
            // gets angular frequencies.
            Vector<double> f = f0.SubVector(frf_ind_start, num_points) * Math.PI * 2;
            Vector<Complex> frf = frf0.SubVector(frf_ind_start, num_points);

            // Return indicated interval for being used in the curve-fitting process
            return (f, frf);
        }

        #endregion

        #region Signal Processing and Filtering Algorithms
        /// <summary>
        /// Computes Frf as in:
        /// TY*CONJ(TX)/TX*CONJ(TX)
        /// where TX = X transformed, 
        /// TY = Y transformed, 
        /// CONJ(TX) = Complex conjugate of transform X
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="fs"></param>
        /// <returns></returns>
        private static (Vector<double> freqs, Vector<Complex> frfComplex, List<Vector<Complex>> frfMatrix ,Vector<Complex> cohComplex) FRF(
            List<double[]> x,
            List<double[]> y,
            double fs,
            enAmplitudeUnits numSourceAmpUnit,
            enAmplitudeUnits numDesiredAmpUnit,
            enAmplitudeUnits denSourceAmpUnit,
            enAmplitudeUnits denDesiredAmpUnit,
            bool polarCalcs = false,
            bool filterFrf = false
        )
        {
            // These checks only write trace messages. Execution continues with the same inputs.
            if (x.Count <= 0 || y.Count <= 0 || x.Count != y.Count)
            {
                Trace.WriteLine("bad Count");
            }

            foreach (double[] d in x)
            {
                if (d.Length == 0)
                {
                    Trace.WriteLine("empty x array");
                }
            }
            foreach (double[] d in y)
            {
                if (d.Length == 0)
                {
                    Trace.WriteLine("empty y array");
                }
            }

            // The length of the first x record sets the bin count and the frequency step for all
            // records.
            int len = x[0].Length;
            int fftLen = len / 2 + 1;
            int count = x.Count;

            // Zero out a complex vector to save our sums
            Vector<Complex> xyFreqV = Vector<Complex>.Build.Dense(fftLen);
            Vector<Complex> xFreqV = Vector<Complex>.Build.Dense(fftLen);
            Vector<Complex> yFreqV = Vector<Complex>.Build.Dense(fftLen);
            Vector<Complex> totalCoh= Vector<Complex>.Build.Dense(fftLen);

            Vector<double> freqsV = Vector<double>.Build.Dense(fftLen);

            List<Vector<Complex>> singleFrFMatrix = new List<Vector<Complex>>();

            Vector<double> totalMag = Vector<double>.Build.Dense(fftLen);
            var polarSum = Vector<Complex>.Build.Dense(fftLen);

            for (int i = 0; i < count; i++)
            {
                try
                {

                    // x records become the denominator spectrum and y records the numerator. The
                    // FRF is therefore y over x: if y = 2x, the cross term is 2|X|² and dividing
                    // by |X|² gives 2 in every bin.
                    Vector<Complex> Gyy = Vector<Complex>.Build.Dense(Mkl16ToComplex(ComputeFFT(x[i])));
                    // The conversion receives the bin spacing fs / len so that it can apply
                    // frequency-dependent unit changes per bin.
                    Gyy = StabilityUnitConversion.Convert(Gyy, denSourceAmpUnit, denDesiredAmpUnit, fs/len);
                    Vector<Complex> Gxx = Vector<Complex>.Build.Dense(Mkl16ToComplex(ComputeFFT(y[i])));
                    Gxx = StabilityUnitConversion.Convert(Gxx, numSourceAmpUnit, numDesiredAmpUnit, fs/len);

                    // This is where we apply a filter (if requested) in the FRF/Stability process.
                    if (filterFrf)
                    {
                        Gxx = FilterFrf(Gxx);
                        Gyy = FilterFrf(Gyy);
                    }

                    // Cross spectrum Y·conj(X). Dividing it by |X|² gives this record's own FRF,
                    // which is stored per record before the spectra are summed.
                    Vector<Complex> tempFrf = Vector<Complex>.op_DotMultiply(Gxx, Gyy.Conjugate());
                    Vector<Complex> autoSpecGyy = Vector<Complex>.op_DotHat(Vector<Complex>.Abs(Gyy), 2);
                    Vector<Complex> autoPowerSpecGyy = Vector<Complex>.op_DotDivide(tempFrf, autoSpecGyy);

                    singleFrFMatrix.Add(autoPowerSpecGyy);


                    // The cross-spectrum phase is accumulated as unit phasors and its magnitude
                    // separately, for polar averaging after the loop.
                    Vector<double> tempFrfPhase = tempFrf.Map(c => c.Phase);
                    for (int j = 0; j < polarSum.Count; j++)
                    {
                        polarSum[j] += Complex.FromPolarCoordinates(1.0, tempFrfPhase[j]);
                    }

                    totalMag += tempFrf.Map(c => c.Magnitude);

                    // Sum them
                    xyFreqV += tempFrf;
                    xFreqV += Vector<Complex>.op_DotHat(Vector<Complex>.Abs(Gxx), 2);
                    yFreqV += autoSpecGyy;
                    totalCoh += autoPowerSpecGyy;
                }
                catch (Exception)
                {
                }
            }

            Vector<Complex> retFFT = Vector<Complex>.Build.Dense(fftLen);

            Vector<Complex> retCOH;


            // Polar mode rebuilds the cross spectrum from the summed magnitudes and the mean
            // phasor direction. The FRF and coherence then use that value in place of the complex
            // sum.
            if (polarCalcs)
            {
                var polarSum2 = Vector<Complex>.Build.Dense(fftLen); ;
                var polarSum_Phase = polarSum.Map(c => c.Phase);
                for (int i = 0; i < polarSum2.Count; i++)
                {
                    polarSum2[i] = Complex.FromPolarCoordinates(totalMag[i], polarSum_Phase[i]);
                }
                retFFT = Vector<Complex>.op_DotDivide(polarSum2, yFreqV);
                retCOH = Vector<Complex>.op_DotDivide(Vector<Complex>.op_DotDivide(Vector<Complex>.op_DotHat(Vector<Complex>.Abs(polarSum2), 2), yFreqV), xFreqV);
            }
            else
            {
                retFFT = Vector<Complex>.op_DotDivide(xyFreqV, yFreqV);
                // Coherence |ΣXY|² / (ΣXX · ΣYY). With a single record this is exactly 1 wherever
                // the spectra are non-zero, so it only carries information when several records
                // are averaged.
                retCOH = Vector<Complex>.op_DotDivide(Vector<Complex>.op_DotDivide(Vector<Complex>.op_DotHat(Vector<Complex>.Abs(xyFreqV), 2), yFreqV), xFreqV);
            }


            // Bin j of a len-point transform lies at j * fs / len: 1 Hz for fs = 1000 and
            // 1000-sample records.
            double freqStep = fs / len;
            for (int j = 0; j < fftLen; j++)
            {
                freqsV[j] = j * freqStep;
            }

            return (freqsV, retFFT, singleFrFMatrix , retCOH);
        }

        /// <summary>
        /// Operational variant. It records per-record FRFs as FRF does, but the returned response
        /// is the mean numerator spectrum magnitude with the phase of the averaged cross spectrum.
        /// It is not divided by the input autospectrum. It always uses polar averaging and has no
        /// per-record exception handling.
        /// </summary>
        private static (Vector<double> freqs, Vector<Complex> frfComplex, List<Vector<Complex>> frfMatrix, Vector<Complex> cohComplex) quasiEvilFRF(
            List<double[]> x,
            List<double[]> y,
            double fs,
            enAmplitudeUnits numSourceAmpUnit,
            enAmplitudeUnits numDesiredAmpUnit,
            enAmplitudeUnits denSourceAmpUnit,
            enAmplitudeUnits denDesiredAmpUnit,
            bool polarCalcs = false,
            bool filterFrf = false)
        {
            int len = x[0].Length;
            int fftLen = len / 2 + 1;
            int count = x.Count;

            Vector<Complex> xyFreqV = Vector<Complex>.Build.Dense(fftLen);
            Vector<double> totalMag = Vector<double>.Build.Dense(fftLen);
            Vector<Complex> polarSum = Vector<Complex>.Build.Dense(fftLen);

            Vector<Complex> aahFreqV = Vector<Complex>.Build.Dense(fftLen);
            Vector<Complex> aayFreqV = Vector<Complex>.Build.Dense(fftLen);
            Vector<double> tempMag = Vector<double>.Build.Dense(fftLen);

            Vector<Complex> retFFT;

            List<Vector<Complex>> singleFrFMatrix = new List<Vector<Complex>>();

            for (int i = 0; i < count; i++)
            {
                Vector<Complex> Gyy = Vector<Complex>.Build.Dense(Mkl16ToComplex(ComputeFFT(x[i])));
                Gyy = StabilityUnitConversion.Convert(Gyy, denSourceAmpUnit, denDesiredAmpUnit, fs / len);
                Vector<Complex> Gxx = Vector<Complex>.Build.Dense(Mkl16ToComplex(ComputeFFT(y[i])));
                Gxx = StabilityUnitConversion.Convert(Gxx, numSourceAmpUnit, numDesiredAmpUnit, fs / len);

                // This is where we apply a filter (if requested) in the FRF/Stability process.
                if (filterFrf)
                {
                    Gyy = FilterFrf(Gyy);
                    Gxx = FilterFrf(Gxx);
                }

                Vector<Complex> tempXY = Vector<Complex>.op_DotMultiply(Gxx, Gyy.Conjugate());
                Vector<Complex> autoSpecYy = Vector<Complex>.op_DotHat(Vector<Complex>.Abs(Gyy), 2);
                Vector<Complex> autoSpecXx = Vector<Complex>.op_DotHat(Vector<Complex>.Abs(Gxx), 2);
                // Per-record FRF, the same ratio as in FRF, kept for the stability fit.
                Vector<Complex> tempFrf = Vector<Complex>.op_DotDivide(tempXY, autoSpecYy);

                singleFrFMatrix.Add(tempFrf);

                totalMag += tempXY.Map(c => c.Magnitude);
                var phase = tempXY.Map(c => c.Phase);
                for (int j = 0; j < polarSum.Count; j++)
                {
                    polarSum[j] += Complex.FromPolarCoordinates(1.0, phase[j]);
                }

                // Sums |Y| per bin. Divided by count below, it gives the returned magnitude:
                // records with |Y| 2 and 4 give 3.
                tempMag += Gxx.Map(c => c.Magnitude);

                // Sum them
                xyFreqV += tempXY;
                aahFreqV += autoSpecXx;
                aayFreqV += autoSpecYy;
            }

            Vector<Complex> retCOH;

            Vector<Complex> polarSum2 = Vector<Complex>.Build.Dense(fftLen);

            tempMag /= count;
            var polarSumPhase = polarSum.Map(c => c.Phase);
            for (int i = 0; i < polarSum2.Count; i++)
            {
                // Cross spectrum rebuilt from summed magnitudes and mean phase. It is used only
                // for coherence.
                polarSum2[i] = Complex.FromPolarCoordinates(totalMag[i], polarSumPhase[i]);
            }

            Vector<Complex> polarSum3 = Vector<Complex>.Build.Dense(fftLen);
            for (int i = 0; i < polarSum3.Count; i++)
            {
                polarSum3[i] = Complex.FromPolarCoordinates(tempMag[i], polarSumPhase[i]);
            }

            retFFT = polarSum3;
            
            // Coherence uses the polar cross spectrum over the summed auto spectra of both
            // channels.
            retCOH = Vector<Complex>.op_DotDivide(Vector<Complex>.op_DotDivide(Vector<Complex>.op_DotHat(Vector<Complex>.Abs(polarSum2), 2), aayFreqV), aahFreqV);
            

            double freqStep = fs / len;


            Vector<double> freqsV = Vector<double>.Build.Dense(fftLen);
            for (int j = 0; j < fftLen; j++)
            {
                freqsV[j] = j * freqStep;
            }

            return (freqsV, retFFT, singleFrFMatrix, retCOH);
        }


        /// <summary>
        /// Copies element by element into System.Numerics.Complex. A null input gives null rather
        /// than an empty array.
        /// </summary>
        public static Complex[] Mkl16ToComplex(MKL_Complex16[] input)
        {
            if (input == null)
            {
                return null;
            }

            Complex[] retVal = new Complex[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                retVal[i] = new Complex(input[i].real, input[i].imag);
            }

            return retVal;
        }


        /// <summary>
        /// The reverse of Mkl16ToComplex, used to pass managed vectors to the native routines. A
        /// null input gives null.
        /// </summary>
        private static MKL_Complex16[] ComplexToMKL16(Complex[] input)
        {
            if (input == null)
            {
                return null;
            }

            MKL_Complex16[] retVal = new MKL_Complex16[input.Length];
            for (int i = 0; i < input.Length; i++)
            {
                retVal[i].real = input[i].Real;
                retVal[i].imag = input[i].Imaginary;
            }

            return retVal;
        }

        /// <summary>
        /// Works on a copy, so the input array is left unchanged. Each sample is shifted by
        /// multiples of 2π until it lies within π of the already unwrapped previous sample. For
        /// [3.0, -3.0], the jump of -6 gets 2π added, giving about 3.283. Empty and single-element
        /// input come back unchanged.
        /// </summary>
        public static double[] UnwrapPhase(double[] data)
        {
            double[] ret = new double[data.Length];
            data.CopyTo(ret, 0);

            for (int i = 1; i < ret.Length; ++i)
            {
                double phaseDif = ret[i] - ret[i - 1];
                do
                {
                    if (phaseDif > Math.PI)
                        ret[i] -= 2.0 * Math.PI;
                    else if (phaseDif < -Math.PI)
                        ret[i] += 2.0 * Math.PI;
                    phaseDif = ret[i] - ret[i - 1];
                } while (Math.Abs(phaseDif) > Math.PI);
            }

            return ret;
        }


        /// <summary>
        /// Builds a window that holds 1 over the leading widthPercent of the record and then falls
        /// off along half a Gaussian. For 1000 points at 10%, indices 0–98 are 1, the Gaussian half
        /// from index 99 falls to 0 by index 199, and the rest stays 0. A width of 50% or more
        /// gives all ones.
        /// </summary>
        public static double[] MakeForceWindow(int winLength, double widthPercent)
        {
            double[] forceWindow = new double[winLength];

            if (widthPercent < 50)
            {
                // Compute the pulse pitch.
                int numPulseRisePoints = (int) (Math.Round(widthPercent * winLength / 100));
                // Index of Max Value
                int indexOfMaxValue = numPulseRisePoints - 1;
                // Store ones in the spots that are under the pulse rise period
                for (int i = 0; i < numPulseRisePoints; i++)
                {
                    forceWindow[i] = 1;
                }

                // The pulse is twice the rise length, so its centre falls at indexOfMaxValue. With
                // fs = 1 and width 2n-1, MakePulse uses all 2n points.
                double[] pulse = MakePulse(numPulseRisePoints * 2, 1, (numPulseRisePoints * 2) - 1);
                // Dividing by the centre value makes the peak exactly 1, which also cancels
                // MakePulse's own unit-norm scaling.
                double midVal = pulse[indexOfMaxValue];

                for (int i = 0; i < pulse.Length; i++)
                {
                    pulse[i] = pulse[i] / midVal;
                }

                double[] subPulse = new double[pulse.Length - indexOfMaxValue];
                for (int i = 0; i < subPulse.Length; i++)
                {
                    subPulse[i] = pulse[indexOfMaxValue + i];
                }

                // Only the falling half, from the peak onward, overwrites the window, starting at
                // the last index of the flat region.
                Array.Copy(subPulse, 0, forceWindow, indexOfMaxValue, subPulse.Length);
            }
            else
            {
                for (int i = 0; i < winLength; i++)
                {
                    forceWindow[i] = 1;
                }
            }

            return forceWindow;
        }

        /// <summary>
        /// Builds a Gaussian bump over the first pW samples and zeros after that, then scales the
        /// whole array to unit Euclidean norm. The bump is centred at index pW/2 - 1 with standard
        /// deviation one third of that centre.
        /// </summary>
        private static double[] MakePulse(int N, double fs, double pulseWidthSecs)
        {
            double[] p = new double[N];
            double[] pPrime = new double[N];
            for (int i = 0; i < N; i++)
            {
                pPrime[i] = i; // Prime is still discrete at this point.
            }

            // Pulse width in samples. An odd count is dropped by one so the centre index is well
            // defined, and a count above N is clamped to N.
            int pW = (int) Math.Round(pulseWidthSecs * fs + 1); // number of points in pulse

            // Bound checking on points in pulse.
            if (pW > N)
            {
                pW = N;
                Console.WriteLine("Warning: Pulse Width Does not fit in window");
            }
            else if (pW % 2 == 1)
            {
                pW = pW - 1;
            }

            double bumpPoint = pPrime[pW / 2 - 1];
            double minValue = double.MaxValue;
            double val;
            // generate the gausian pulse.
            for (int i = 0; i < pW; i++)
            {
                // Values are spread so that the ends of the pulse lie about 3 standard deviations
                // from the centre.
                val = (pPrime[i] - bumpPoint) / (bumpPoint / 3.0);
                p[i] = Math.Exp(-val * val / 2.0);
                if (p[i] < minValue)
                {
                    minValue = p[i];
                }
            }

            for (int i = 0; i < pW; i++)
            {
                // Subtracting the smallest bump value makes the lowest edge sample exactly 0, so
                // the pulse joins the zero tail without a step.
                p[i] = p[i] - minValue;
            }

            for (int i = pW; i < N; i++)
            {
                p[i] = 0; // Set the Zero samples after the pulse.
            }

            // Normalization
            double denom = GramianSqrt(p);
            for (int i = 0; i < p.Length; i++)
            {
                p[i] = p[i] / denom;
            }

            return p; // Return the pulse.
        }

        /// <summary>
        /// A 1×n row times its transpose is a 1×1 matrix holding the sum of squares. Its pointwise
        /// square root is the Euclidean norm, for example 5 for [3, 4].
        /// </summary>
        private static double GramianSqrt(double[] input)
        {
            Matrix<double> A = Matrix<double>.Build.Dense(1, input.Length, input);
            Matrix<double> AT = A.Transpose();
            var asym = A * AT;
            var resultAsym = Matrix<double>.Sqrt(asym);
            return resultAsym.At(0, 0);
        }
        #endregion

        #region Window Making

        /// <summary>
        /// Gives exp(-t) with decay chosen so the last sample equals endPercent/100. For 10% the
        /// rate R = ln 10 ≈ 2.303, and for 5 points tau ≈ 0.576, so the samples run from 1.0 down
        /// to 0.1. An endPercent of 100 or more gives all ones.
        /// </summary>
        public static double[] MakeExponentialWindow(int winLength, double endPercent)
        {
            // Create an array of the exponential window.
            double[] expWin = new double[winLength]; // Output Damping Window.
            if (endPercent < 100)
            {
                double R = -Math.Log(endPercent / 100.0);

                double[] t = new double[winLength]; // Time vector.
                double tau = R / (winLength - 1); // decay factor.

                for (int ii = 0; ii < t.Length; ii++)
                {
                    t[ii] = ii * tau; // Indices of t.
                    expWin[ii] = Math.Exp(-t[ii]);
                }
            }
            else
            {
                // Allowing no exponential decay.
                for (int i = 0; i < winLength; i++)
                {
                    expWin[i] = 1;
                }
            }

            return expWin; // Return the exponential window.
        }

        /// <summary>
        /// Values run from 0 at both ends to 2 at the centre, twice the 0.5·(1 − cos) form, so
        /// amplitudes scaled by this window carry that factor of 2.
        /// </summary>
        public static double[] MakeHanningWindow(int length)
        {
            double[] win = new double[length];

            for (int i = 0; i < length; i++)
            {
                win[i] = 1.0 - Math.Cos(2.0 * Math.PI * i / (length - 1));
            }

            return win;
        }
        #endregion

        #region Unit Conversions
        /// <summary>
        /// Amplitude to dB: 10 becomes 20 dB and 0.1 becomes -20 dB. Zero gives negative infinity
        /// and a negative value gives NaN.
        /// </summary>
        public static double[] ConvertToLog(double[] linearData)
        {
            double[] output = new double[linearData.Length];
            for (int i = 0; i < linearData.Length; i++)
            {
                output[i] = 20 * Math.Log10(linearData[i]);
            }
            return output;
        }

        /// <summary>
        /// Float version of the same 20·log10 conversion. It computes in double and casts each
        /// result back to float.
        /// </summary>
        public static float[] ConvertToLog(float[] linearData)
        {
            float[] output = new float[linearData.Length];
            for (int i = 0; i < linearData.Length; i++)
            {
                output[i] = (float)(20 * Math.Log10(linearData[i]));
            }
            return output;
        }
        #endregion

        #region Resampling / Upsampling / Downsampling
        /// <summary>
        /// Static switch that selects the native Upsample path in ResampleData. It is initialized
        /// to true here.
        /// </summary>
        private static bool newUpsample = true;

        /// <summary>
        /// The output length is the input length scaled by outRate/inRate, so 256 samples from 1000
        /// to 4000 Hz give 1024. outSize is passed by address to Upsample, but the returned array
        /// keeps the length allocated here.
        /// </summary>
        public static float[] ResampleData(uint multiplier, float inRate, float outRate, float[] input)
        {
            int inSize = input.Length;
            int outSize = (int)((double)(outRate / inRate) * inSize);
            float[] output = new float[outSize];

            if (newUpsample)
            {
                unsafe
                {
                    fixed (float* pInput = input, pOutput = output)
                    {
                        Upsample(multiplier, pInput, (uint)inSize, pOutput, (uint*)&outSize);
                    }
                }
            }
            else
            {
                unsafe
                {
                    fixed (float* pInput = input, pOutput = output)
                    {
                        Resample((int)inRate, (int)outRate, pInput, inSize, pOutput);
                    }
                }
            }

            return output;
        }

        /// <summary>
        /// Emits one average per block of round(inRate/outRate) samples. From 10000 to 1000 Hz each
        /// output averages 10 inputs. limitToExp averages only the first mSecExp milliseconds of
        /// each block, clamped to between 1 sample and the whole block.
        /// </summary>
        public static double[] DownsampleData(double inRate, double outRate, double[] input, int startAt = 0, bool limitToExp = false, double mSecExp = 1, int offset = 0)
        {
            // Upsampling is rejected. Equal rates are allowed and give a factor of 1.
            if (inRate < outRate)
                throw new Exception("ModalCalculations.DownsampleData - outRate > inRate");

            double decimationFactor = Math.Round(inRate / outRate);
            double avgElements = decimationFactor;

            if (limitToExp)
            {
                double mSecPerSample = 1000 / inRate;
                avgElements = Math.Round(mSecExp / mSecPerSample);
                if (avgElements < 1) avgElements = 1;
                if (avgElements > decimationFactor) avgElements = decimationFactor;
            }

            List<double> outList = new List<double>();

            double avg;
            try
            {
                // The loop stops while a full block still fits. With 100 samples, a factor of 10
                // and zero start and offset, i runs 0, 10, …, 80, giving 9 outputs.
                for (int i = startAt; i + decimationFactor + offset < input.Length;
                    i += (int)decimationFactor)
                {
                    avg = 0;
                    for (int j = 0; j < avgElements; j++)
                    {
                        avg += input[i + offset + j] / avgElements;
                    }

                    outList.Add(avg);
                }
            }
            catch (Exception)
            {
                // On an exception the averages collected so far are still returned.
                Trace.WriteLine("bummer");
            }

            return outList.ToArray();
        }
        #endregion

        #region DLL Imports
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int FFT(double* input, int numSamples, MKL_Complex16* output);

        /// <summary>
        /// Called with averageLen 3 from ComputeFRF. pSamplesOut points to a count that the native
        /// side may update.
        /// </summary>
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe bool MovingAverageFilter(uint averageLen, double* pIn, uint samplesIn, double* pOut, uint* pSamplesOut);

        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe bool Fir1DFilter(double* taps, uint tapLen, double* pIn, uint samplesIn, double* pOut, uint* pSamplesOut);

        /// <summary>
        /// Writes its stability result as a protobuf file at filename. It is the only native call
        /// whose result reaches managed code through the file system rather than through pointers.
        /// </summary>
        [DllImport("ModalCalcLib.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe int ComputeStability(string filename, MKL_Complex16* frf,
            MKL_Complex16* frfMatrix, int cols, double* w, int numSamples, int startOrder,
            int endOrder, double tolerance, int repeatedPoles, double toleranceFreq,
            double toleranceDamping, bool covarianceWeight, bool jointFRFfit);

        /// <summary>
        /// Rate-based resampling. ResampleData uses it only when newUpsample is false.
        /// </summary>
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe bool Resample(int inRate, int outRate, float* pIn, int samplesIn, float* pOut);

        /// <summary>
        /// Integer-factor upsampling used by ResampleData. pSamplesOut points to the caller's
        /// output length.
        /// </summary>
        [DllImport("CalculationsOptimized.dll", CallingConvention = CallingConvention.StdCall)]
        public static extern unsafe bool Upsample(uint multiplier, float* pIn, uint samplesIn, float* pOut,
            uint* pSamplesOut);
        #endregion
        #endregion
    }
}
