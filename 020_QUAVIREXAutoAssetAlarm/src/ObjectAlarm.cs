/*
 * Holds the alert and fault definitions for one segmented object and evaluates them against a
 * motion map inside that object's mask. Definitions are added with NewAlarm or NewPipeAlarm.
 * CalculateAlarm runs every fault before any alert and returns at the first one that trips or
 * fails. EvaluateAlarm handles piping checks from the masked maximum spectrum and all other checks
 * from a composite statistic scaled as in AutoAssetAlarm.
 */
using System;
using System.Collections.Generic;
using Emgu.CV;
using QUAVIREX.Calculations.MotionMap;
using QUAVIREX.Common;
using QUAVIREX.Segmentation;
using enMeasurementType = QUAVIREX.AutoAssetAlarm.MeasurementType;

namespace QUAVIREX.AutoAssetAlarm
{
  public class ObjectAlarm
  {
    private SegmentationResult _prediction;
    private int _id;
    private string _name;
    private List<AlarmMeasurement> _alerts = new List<AlarmMeasurement>();
    private List<AlarmMeasurement> _faults = new List<AlarmMeasurement>();

    public ObjectAlarm(int id, string name, SegmentationResult prediction)
    {
      _id = id;
      _name = name;
      _prediction = prediction;
    }

    /// <summary>
    /// Thresholds of 0 or below are ignored, so they never create an alarm. Any alarm type other
    /// than Alert is filed as a fault.
    /// </summary>
    public void NewAlarm(AlarmType alarm, MeasurementType measurement, DirectionType direction, enCalculationType calculation, float threshold, SpatialFilteringType spatialFilter = SpatialFilteringType.None, int spatialFilterKernel = 3,
                        CompositeType compositeType = CompositeType.AbsoluteMax, float compositeParameter = 0, int spectraStartBin = -1, int spectraEndBin = -1)
    {
      if (threshold <= 0)
        return;

      AlarmMeasurement newAlarm = new AlarmMeasurement(alarm, measurement, direction, calculation, threshold, spatialFilter, spatialFilterKernel, compositeType, compositeParameter, spectraStartBin, spectraEndBin);

      if (alarm == AlarmType.Alert)
        _alerts.Add(newAlarm);
      else
        _faults.Add(newAlarm);
    }

    /// <summary>
    /// Adds one piping alert and one piping fault with threshold 0, bypassing NewAlarm's threshold
    /// check. The piping path applies its own limits and never reads the threshold.
    /// </summary>
    public void NewPipeAlarm()
    {
      AlarmMeasurement newAlarm = new AlarmMeasurement(AlarmType.Alert, MeasurementType.Velocity, DirectionType.All, enCalculationType.PipingEI3160, 0.0F, SpatialFilteringType.None, 3,
                                                       CompositeType.AbsoluteMax, 0.0F, -1, -1);
      _alerts.Add(newAlarm);

       newAlarm = new AlarmMeasurement(AlarmType.Fault, MeasurementType.Velocity, DirectionType.All, enCalculationType.PipingEI3160, 0.0F, SpatialFilteringType.None, 3,
                                                       CompositeType.AbsoluteMax, 0.0F, -1, -1);

      _faults.Add(newAlarm);
    }

    /// <summary>
    /// Returns the alarm level together with the value and definition that decided it. Faults are
    /// checked first, so an object that trips both reports Fault. A negative value stops the check
    /// with None. When nothing trips, the level is Normal with the last evaluated value and
    /// definition; with no definitions at all, it stays None with 0 and null.
    /// </summary>
    public (AlarmType, float, AlarmMeasurement?) CalculateAlarm(TensorMotionMapManaged? tmm)
    {
      if (tmm == null)
        return (AlarmType.None, 0, null);

      // The object's mask is converted once and reused for every evaluation.
      Mat matMask = SegmentationPredictor.BitmapToMatMask(_prediction.Mask);
      AlarmType fullAlarm = AlarmType.None;
      float firstBadValue = 0;
      AlarmMeasurement? firstBadMeasurement = null;

      for (int i = 0; i < _faults.Count; i++)
      {
        (bool, float) eval = EvaluateAlarm(tmm, _faults[i], matMask);
        firstBadValue = eval.Item2;
        firstBadMeasurement = _faults[i];

        if (firstBadValue < 0)
          return (AlarmType.None, firstBadValue, firstBadMeasurement);
        else if (eval.Item1)
          return (AlarmType.Fault, firstBadValue, firstBadMeasurement);
        else
          fullAlarm = AlarmType.Normal;
      }

      // Example: a fault threshold of 1.0 with a value of 0.8 does not trip; an alert threshold of
      // 0.5 with the same 0.8 then returns Alert and 0.8.
      for (int i = 0; i < _alerts.Count; i++)
      {
        (bool, float) eval = EvaluateAlarm(tmm, _alerts[i], matMask);
        firstBadValue = eval.Item2;
        firstBadMeasurement = _alerts[i];

        if (firstBadValue < 0)
          return (AlarmType.None, firstBadValue, firstBadMeasurement);
        else if (eval.Item1)
          return (AlarmType.Alert, firstBadValue, firstBadMeasurement);
        else
          fullAlarm = AlarmType.Normal;
      }

      return (fullAlarm, firstBadValue, firstBadMeasurement);
    }
    public string Name
    {
      get
      {
        return _name;
      }
    }

    public int ID
    {
      get 
      {
        return _id;
      } 
    }

    public SegmentationResult Prediction
    {
      get { return _prediction; }
    }

    /// <summary>
    /// Returns whether meas trips and the value that was compared; -1 marks a piping evaluation
    /// that produced no usable spectrum.
    /// </summary>
    private (bool, float) EvaluateAlarm(TensorMotionMapManaged tmm, AlarmMeasurement meas, Mat maskMat)
    {
      //Special Piping Case
      if (meas.Calculation == enCalculationType.PipingEI3160)
      {
        float[] measurements = new float[tmm.FreqBins()];
        uint measType = (uint)meas.Measurement;
        uint direction = (uint)meas.Direction;

        // Piping checks reject RMS with -1, which CalculateAlarm turns into None.
        if (measType == (uint)enMeasurementType.RMS)
          return (false, -1);

        // Get max PSD values of the object.
        if (tmm.MaxSpectrum(measType, direction, measurements, maskMat))
        {
          // Each bin of the masked maximum spectrum is divided by √2 before the piping limits are
          // applied. A false return from MaxSpectrum yields -1.
          measurements = Array.ConvertAll<float, float>(measurements, value => value / (float)Math.Sqrt(2));
        }
        else
          return (false, -1);


        if (meas.Alarm == AlarmType.Alert)
        {
          // The piping limit routines trip the alarm when they return a positive value. Alarm
          // types other than Alert and Fault return (false, 0).
          float consecValue = PipingAlarmLimits.ApplyAlertLimits(measurements, tmm.DeltaFreq());
          return (consecValue > 0, consecValue);

        }
        else if (meas.Alarm == AlarmType.Fault)
        {
          float consecValue = PipingAlarmLimits.ApplyFaultLimits(measurements, tmm.DeltaFreq());
          return (consecValue > 0, consecValue);
        }

        return (false, 0);
      }

      TensorMotionMapManaged.CompositeMapType mapType;
      // Unknown composite and filter types fall back to AbsoluteMax and no pre-filter.
      mapType = (meas.Calculation == enCalculationType.SpectrumOverall) ? TensorMotionMapManaged.CompositeMapType.CompositeOverall : TensorMotionMapManaged.CompositeMapType.Map;

      TensorMotionMapManaged.CompositeStatisticType compCalcType;
      switch (meas.Composite)
      {
        case CompositeType.AbsoluteMax:
          compCalcType = TensorMotionMapManaged.CompositeStatisticType.AbsoluteMax;
          break;

        case CompositeType.StdDevAboveMean:
          compCalcType = TensorMotionMapManaged.CompositeStatisticType.StandardDeviationAboveMean;
          break;

        case CompositeType.Median:
          compCalcType = TensorMotionMapManaged.CompositeStatisticType.Median;
          break;
 
        case CompositeType.InterQuartileRange:
          compCalcType = TensorMotionMapManaged.CompositeStatisticType.InterQuartileRange;
          break;
        default:
          compCalcType = TensorMotionMapManaged.CompositeStatisticType.AbsoluteMax;
          break;

      }

      TensorMotionMapManaged.MapDataPreFilter preFilter;
      switch (meas.SpatialFilter)
      {
        case SpatialFilteringType.None:
          preFilter = TensorMotionMapManaged.MapDataPreFilter.PreFilterNone;
          break;
        case SpatialFilteringType.Median:
          preFilter = TensorMotionMapManaged.MapDataPreFilter.PreFilterMedian;
          break;
        case SpatialFilteringType.Gaussian:
          preFilter = TensorMotionMapManaged.MapDataPreFilter.PreFilterGaussian;
          break;
        default:
          preFilter = TensorMotionMapManaged.MapDataPreFilter.PreFilterNone;
          break;

      }

      float measurement;
      measurement = tmm.CompositeStatistic(mapType, compCalcType, meas.CompositeParam, (uint)meas.Measurement, (uint)meas.Direction, maskMat, preFilter, (uint)meas.SpatialFilterKernel,
                                           meas.SpectraStartBin, meas.SpectraEndBin);

      // Map types ordered before CompositeOverall halve RMS values, and composite overall values
      // are multiplied by √2, matching AutoAssetAlarm.
      if (mapType < TensorMotionMapManaged.CompositeMapType.CompositeOverall)
      {
        if (meas.Measurement == enMeasurementType.RMS)
          measurement /= 2;
      }
      else if (mapType == TensorMotionMapManaged.CompositeMapType.CompositeOverall)
      {
        measurement *= (float)Math.Sqrt(2);
      }

      // Equality trips the alarm: a measurement of exactly 0.5 against a threshold of 0.5 returns
      // true.
      return (measurement >= meas.Threshold, measurement);
    }
  }
}
